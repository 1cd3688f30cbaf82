-- Tables of the results database (see SimulationDA).
CREATE TABLE IF NOT EXISTS simulation (
    id serial PRIMARY KEY,
    description text NOT NULL,
    fitness double precision
);

CREATE TABLE IF NOT EXISTS process (
    id serial PRIMARY KEY,
    sim_id integer NOT NULL REFERENCES simulation (id),
    process_id integer NOT NULL,
    task_id text NOT NULL,
    release_time integer NOT NULL,
    deadline integer NOT NULL,
    completed_time integer NOT NULL,
    response_time integer NOT NULL
);

CREATE TABLE IF NOT EXISTS thread (
    id serial PRIMARY KEY,
    sim_id integer NOT NULL REFERENCES simulation (id),
    process_id integer NOT NULL,
    thread_id integer NOT NULL,
    release_time integer NOT NULL,
    start_time integer NOT NULL,
    completed_time integer NOT NULL,
    cpu_time integer NOT NULL,
    migrations integer NOT NULL,
    cpus text NOT NULL
);
